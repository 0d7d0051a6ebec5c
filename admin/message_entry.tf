<html>
<head>
<title>fenvozo administration - Message</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Message</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="message_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Error code</td><td><input type="text" name="error_code" value="%error_code%" size="10"></td></tr>
<tr><td>Title</td><td><input type="text" name="title" value="%title%" size="40"></td></tr>
<tr><td>Message</td><td><textarea name="message" rows="4" cols="50">%message%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
