<html>
<head>
<title>fenvozo administration - Work group server</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Work group server</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="workgroup_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Protocol</td><td><label><input type="radio" name="protocol" value="http" %protocol_http%> http</label> <label><input type="radio" name="protocol" value="https" %protocol_https%> https</label></td></tr>
<tr><td>Server address</td><td><input type="text" name="server_address" value="%server_address%" size="40"></td></tr>
<tr><td>Port</td><td><input type="text" name="port" value="%port%" size="10"></td></tr>
<tr><td>Username</td><td><input type="text" name="username" value="%username%" size="40"></td></tr>
<tr><td>Password</td><td><input type="password" name="password" value="%password%" size="40"></td></tr>
<tr><td>Verify password</td><td><input type="password" name="vpassword" value="%vpassword%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
