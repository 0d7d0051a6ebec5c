<html>
<head>
<title>fenvozo administration - Access right</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Access right</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="right_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Access right</td><td><input type="text" name="access_right" value="%access_right%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
