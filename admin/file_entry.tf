<html>
<head>
<title>fenvozo administration - Access log template</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Access log template</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="template_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Name</td><td><input type="text" name="name" value="%name%" size="40"></td></tr>
<tr><td>Template</td><td><textarea name="template" rows="4" cols="50">%template%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
